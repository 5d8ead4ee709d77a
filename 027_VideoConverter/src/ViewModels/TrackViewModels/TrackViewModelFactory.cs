using System;
using Analytics;
using Common;
using Common.Tools;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.Tracks;
using VideoConverter.Models.DownloadURL;

namespace VideoConverter.ViewModels.TrackViewModels
{
    /// <summary>
    /// Makes the track list's row for a track, by the track's kind.
    /// </summary>
    public class TrackViewModelFactory
    {
        private readonly IEnvironmentProvider _environmentProvider;
        private readonly ApplicationSettings _applicationSettings;
        private readonly IAnalytics _analytics;

        public TrackViewModelFactory(IEnvironmentProvider environmentProvider, ApplicationSettings applicationSettings, IAnalytics analytics)
        {
            _environmentProvider = environmentProvider;
            _applicationSettings = applicationSettings;
            _analytics = analytics;
        }

        public virtual TrackViewModel Create(Track track)
        {
            bool join = JoinSettings.Join;
            switch (track)
            {
                case AudioTrack audioTrack:
                    return new AudioTrackViewModel(audioTrack, join, null, _environmentProvider, _applicationSettings, _analytics, null, null);
                case SlideShowTrack slideShowTrack:
                    return new SlideShowTrackViewModel(slideShowTrack, join, null, _environmentProvider, _applicationSettings, _analytics, null, null);
                case VideoTrack videoTrack:
                    return new VideoTrackViewModel(videoTrack, join, null, _environmentProvider, null, null, _applicationSettings, _analytics, null, null);
                case URLPlayListTrack playListTrack:
                    return new URLPlaylistTrackViewModel(playListTrack, playListTrack.Title, null, join, null, _environmentProvider, _applicationSettings, null, null,
                        _analytics, null, null);
                case URLTrackBase urlTrack:
                    return new UrlTrackViewModel(urlTrack, urlTrack.Title, null, join, null, _environmentProvider, _applicationSettings, null, null, _analytics, null, null);
                default:
                    throw new ArgumentException("No track row for " + track.GetType().Name, "track");
            }
        }
    }
}
