using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ConverterCommon.DataConverters;
using ConverterCommon.Models;
using ConverterCommon.Models.Tracks;
using FMMediaSourceLib;
using FMTransformBaseLib;
using NLog;

namespace VideoConverter.Tools.WorkingProject
{
    /// <summary>
    /// Turns the tracks of a saved project back into tracks: files that are gone are skipped, URLs are parsed again.
    /// </summary>
    public class AdderFromWorkingProject
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public void AddFilesFromWorkingProject(WorkingProject.WorkingProjectList project, Action<Track> trackOpened, Action<SlideShowTrack> photoProjectOpened,
            Action<DVDTitleTrack> dvdProjectOpened, Action<URLTrackBase> urlOpened, ParseManager parseManager)
        {
            foreach (var item in project.TrackList)
            {
                try
                {
                    if (item is WorkingProject.DVDTrackProject dvdProject)
                    {
                        if (Directory.Exists(dvdProject.FilePath))
                        {
                            var track = new DVDTitleTrack { DVDFolder = dvdProject.FilePath, TitleID = dvdProject.DVDTitleID };
                            RestoreVideoTrack(track, dvdProject);
                            dvdProjectOpened(track);
                        }
                    }
                    else if (item is WorkingProject.VideoTrackProject videoProject)
                    {
                        var track = new VideoTrack();
                        if (OpenFile(track, videoProject.FilePath))
                        {
                            track.FileName = videoProject.FilePath;
                            RestoreVideoTrack(track, videoProject);
                            trackOpened(track);
                        }
                    }
                    else if (item is WorkingProject.AudioTrackProject audioProject)
                    {
                        var track = new AudioTrack();
                        if (OpenFile(track, audioProject.FilePath))
                        {
                            track.FileName = audioProject.FilePath;
                            track.Title = audioProject.Title;
                            track.IsEdited = audioProject.IsTrackEdited;
                            // -1 marks the user's own picture; any other index is a visualisation preset.
                            track.IsImageVisualization = audioProject.VisualizationIndex == -1;
                            if (track.IsImageVisualization)
                                track.ImageFileName = audioProject.ImageFilePath;
                            else if (audioProject.VisualizationIndex < AudioTrack.VisualisationPresetList.Count)
                                track.VisualizationIndex = audioProject.VisualizationIndex;
                            trackOpened(track);
                        }
                    }
                    else if (item is WorkingProject.SlideShowTrackProject slideShowProject)
                    {
                        var track = new SlideShowTrack { Title = slideShowProject.Title, Panoram = slideShowProject.IsPanoram };
                        List<string> errorFileNames;
                        track.AddPhotos(slideShowProject.FileList, out errorFileNames);
                        if (track.ImageFileNameList.Count == 0)
                            continue;
                        foreach (var audioPath in slideShowProject.AudioPathCollection ?? Enumerable.Empty<string>())
                            track.AudioFileNameCollection.Add(audioPath);
                        track.IsAudio = slideShowProject.AudioIndex >= 0 && slideShowProject.AudioIndex < track.AudioFileNameCollection.Count;
                        if (track.IsAudio)
                            track.AudioFileName = track.AudioFileNameCollection[slideShowProject.AudioIndex];
                        track.Interval = TimeSpan.FromMilliseconds(slideShowProject.Interval);
                        photoProjectOpened(track);
                    }
                    else if (item is WorkingProject.URLTrackProject urlProject)
                    {
                        parseManager.Parse(urlProject.URL, Options.Instance.UseCUDA, urlOpened);
                    }
                }
                catch (Exception e)
                {
                    Logger.ErrorException("A track of the project could not be restored", e);
                }
            }
        }

        private static bool OpenFile(Track track, string fileName)
        {
            MediaSource source = new MediaSourceFile();
            if (string.IsNullOrEmpty(fileName) || source.Open(fileName) != 0)
                return false;
            SetMediaSource(track, source);
            return true;
        }

        /// <summary>
        /// Gives the track its opened file: duration, formats (the file's video format keeps its sample aspect) and, for a
        /// video, its original duration and the file's audio tracks.
        /// </summary>
        internal static void SetMediaSource(Track track, MediaSource source)
        {
            track.MediaSource = source;
            track.Duration = ((IMediaSourceStreams)source).Duration.Convert();
            track.VideoFormat = source.GetTrackCodecFormat(FM_TRACK_TYPE.FM_TRACK_VIDEO, 0) as WelroTo.FormatCodecVideo;
            track.VideoFormatWithAspect = track.VideoFormat;
            track.AudioFormat = source.GetTrackCodecFormat(FM_TRACK_TYPE.FM_TRACK_AUDIO, 0) as WelroTo.FormatCodecAudio;
            if (track is VideoTrack video)
            {
                video.OriginalDuration = track.Duration;
                for (int i = 0; i < source.GetTrackCount(FM_TRACK_TYPE.FM_TRACK_AUDIO); i++)
                    video.CollectionAudioProps.Add(source.GetTrackCodecFormat(FM_TRACK_TYPE.FM_TRACK_AUDIO, i));
            }
        }

        private static void RestoreVideoTrack(VideoTrack track, WorkingProject.VideoTrackProject project)
        {
            track.Title = project.Title;
            foreach (var audioPath in project.AudioCollection ?? Enumerable.Empty<string>())
            {
                MediaSource audio = new MediaSourceFile();
                if (audio.Open(audioPath) == 0)
                    track.CollectionAudioProps.Add(audio);
            }
            if (project.AudioCollectionIndex < track.CollectionAudioProps.Count)
                track.CurrentAudioIndex = project.AudioCollectionIndex;

            foreach (var subtitles in project.SubtitleCollection ?? Enumerable.Empty<string>())
                track.Subtitles.AddExternalSubtitles(subtitles);
            track.Subtitles.SelectedIndex = project.SubtitleIndex;
            track.Subtitles.FontFamily = project.SubtitlesFontFamily;
            track.Subtitles.FontSize = project.SubtitlesFontSize;

            track.RotateMode = (FM_TRANSFORM_ROTATE)project.EditRotate;
            track.DeleteInterval = new DeleteInterval();
            foreach (var interval in project.DeleteInterval ?? Enumerable.Empty<WorkingProject.DeleteIntervalProject>())
                track.DeleteInterval.AddInterval(interval.StartTime, interval.EndTime);
            track.MediaSource?.SetDeleteInterval(track.DeleteInterval);
            track.Duration = track.DeleteInterval.Source2Result(track.Duration.Convert()).Convert();
            track.IsEdited = project.IsTrackEdited;
            track.IsFrameCropped = project.IsFrameCropped;
            track.IsFrameCroppedManually = project.IsFrameCroppedManually;
        }
    }
}
