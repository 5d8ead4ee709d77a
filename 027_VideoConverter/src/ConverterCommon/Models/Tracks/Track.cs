using System;
using System.Collections.Generic;
using System.Linq;
using WelroTo;

namespace ConverterCommon.Models.Tracks
{
    /// <summary>
    /// A source the user added; Tracks holds the job's tracks in the order shown.
    /// </summary>
    public abstract class Track
    {
        public static List<Track> Tracks { get; } = new List<Track>();

        public static IEnumerable<URLTrackBase> YoutubeTracks => Tracks.OfType<URLTrackBase>().Where(t => t.LinkInfo != null && t.LinkInfo.m_siteID == AlvaLin.SiteID.YOUTUBE_COM);

        public enum CanUploadStatus
        {
            Yes,
            DVD
        }

        /// <summary>
        /// Titles of a DVD are not uploaded: DVD while the list holds one.
        /// </summary>
        public static CanUploadStatus UploadStatus
        {
            get { return Tracks.Exists(t => t is DVDTitleTrack) ? CanUploadStatus.DVD : CanUploadStatus.Yes; }
        }

        public virtual string Title { get; set; }

        public virtual TimeSpan Duration { get; set; }

        public string OutputFileName { get; set; }

        /// <summary>
        /// Set once the user changed the track in its editor.
        /// </summary>
        public bool IsEdited { get; set; }

        public bool HasNewCodec { get; set; }

        public virtual FormatCodecVideo VideoFormat { get; set; }

        public virtual FormatCodecAudio AudioFormat { get; set; }

        public FormatCodecVideo VideoFormatWithAspect { get; set; }

        public FormatCodecVideo OutputVideoFormat { get; set; }

        public FormatCodecAudio OutputAudioFormat { get; set; }

        public FMMediaSourceLib.MediaSource MediaSource { get; set; }

        public enum AutoCropState
        {
            NotCalced,
            Ready,
            AutoCropCalculating,
            AutoCropCalculated,
            Done = AutoCropCalculated
        }

        public AutoCropState AutoCropCalcState { get; set; }

        /// <summary>
        /// The track's picture: from its media (Preview) or a stand-in picture (Default).
        /// </summary>
        public System.Drawing.Bitmap Thumbnail { get; private set; }

        public ThumbnailKind ThumbnailKind { get; private set; }

        public void SetDefaultThumbnail(System.Drawing.Bitmap image)
        {
            Thumbnail = image;
            ThumbnailKind = ThumbnailKind.Default;
        }

        public void SetMediaSourceThumbnail(System.Drawing.Bitmap image)
        {
            Thumbnail = image;
            ThumbnailKind = ThumbnailKind.Preview;
        }

        public void SetMediaSourceOrDefaultThumbnail(System.Drawing.Bitmap image, System.Drawing.Bitmap defaultImage)
        {
            if (image != null)
                SetMediaSourceThumbnail(image);
            else
                SetDefaultThumbnail(defaultImage);
        }
    }
}
