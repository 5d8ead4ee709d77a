using System;
using AlvaLin;
using ConverterCommon.Models.ConvertSettings;
using WelroTo;

namespace ConverterCommon.Models.Tracks
{
    /// <summary>
    /// A track to be downloaded from a media site before it is converted.
    /// </summary>
    public abstract class URLTrackBase : Track, IParseble
    {
        public enum DetectResultType
        {
            None,
            Ok,
            OK = Ok,
            Completed = Ok,
            ReadyToDownload = Ok,
            detectSucceded = Ok,
            ContainsVideo = Ok,
            VideoSingle,
            MusicSingle,
            Warning,
            ContainsNoVideo,
            NeedDetectTracks,
            Queue,
            Checking,
            SupportedSite,
            KnownMediaSite
        }

        protected string _title;
        protected TimeSpan _duration;
        protected bool _useCuda;

        protected URLTrackBase()
        {
            VideoFormat = new FormatCodecVideo();
            VideoFormatWithAspect = new FormatCodecVideo();
        }

        public override string Title
        {
            get { return _title; }
            set { _title = value; }
        }

        public override TimeSpan Duration
        {
            get { return _duration; }
            set { _duration = value; }
        }

        public MediaSiteParser Parser { get; set; }

        public SingleVideoInfo LinkInfo { get; set; }

        public string URLPath { get; set; }

        /// <summary> Where the download is written (set by the manager in the temp folder). </summary>
        public string FileName { get; set; }

        public DetectResultType DetectResult { get; set; }

        public bool IsAdultVideo { get; set; }

        public virtual bool IsPlaylistTrack
        {
            get { return false; }
        }

        public abstract void FillProperties(SettingsBase cProps);

        public abstract bool IsCalculating();
    }
}
