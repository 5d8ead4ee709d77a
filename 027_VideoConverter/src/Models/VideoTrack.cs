/*
 * Wraps one opened media file as a conversion track. CreateVideoTrack builds a COM media source on
 * the WPF dispatcher thread, opens the file and checks that it has a video track. InitTrack then
 * gathers the audio formats and subtitle sources, leaves only the first audio track and the first
 * video track enabled, reads the picture size and sample aspect, and creates a delete-interval
 * object. The audio and subtitle lists each end with a null entry, and the current indexes point
 * into them. When a 90- or 270-degree rotation bit is set, the size and aspect getters swap their
 * axes. Duration and UpdateImage apply this track's delete interval to a media source before
 * reading from it. Dispose releases every COM object the track holds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using Common.Utils;
using ExceptionsLib;
using FMEncoderLib;
using WelroTo;
using FMMediaSourceLib;
using FMProfileManagerLib;
using FMTransformBaseLib;
using VideoConverter.DataConverters;
using VideoConverter.Views;

namespace VideoConverter.Models
{

    #region Track Class

    /// <summary>
    /// Video or Audio track.
    /// It is simular to MediaSource, but with some extentions for more comfort work in app
    /// </summary>
    public class VideoTrack : Track
    {
        #region Class members

        #region Audio Props

        /// <summary>
        /// Holds the embedded subtitle formats first, then the external subtitle files opened as
        /// MediaSourceFile, and finally one null entry.
        /// </summary>
        private List<object> m_CollectionSubtitles;
        /// <summary>
        /// Index into m_CollectionSubtitles. InitTrack sets it to the trailing null entry.
        /// </summary>
        private int m_CurrentSubtitleIndex;
        /// <summary>
        /// Holds one FormatCodecAudio per embedded audio track plus a trailing null entry.
        /// UpdateAudioCollection can replace it with a list that holds MediaSourceFile entries.
        /// </summary>
        private List<object> m_CollectionAudioProps;
        /// <summary>
        /// True when the file has fewer than two embedded audio tracks.
        /// </summary>
        private bool m_SingleAudioTrack;
        private int m_CurrentAudioIndex;
        /// <summary>
        /// Delete-interval COM object owned by this track. It is set on a media source only for the
        /// time of a Duration read or a preview render.
        /// </summary>
        private DeleteInterval m_DeleteInterval;
        #endregion

        private FormatCodecVideo m_VideoProps;
        /// <summary>
        /// Display size. InitTrack may stretch it to match the frame aspect; m_OriginalWidth and
        /// m_OriginalHeight keep the raw coded size.
        /// </summary>
        private int m_Width;
        private int m_Height;
        private int m_OriginalWidth;
        private int m_OriginalHeight;
        private int m_SampleAspectX;
        private int m_SampleAspectY;      
        private string m_FileName;
        private FM_TRANSFORM_ROTATE m_RotateMode;
        private TimeSpan m_OriginalDuration;

        /// <summary>
        /// Rotation values that are not named in the enum. UpdateImage treats them as quarter turns
        /// that change the aspect.
        /// </summary>
        private const FM_TRANSFORM_ROTATE RotateMode90Mirrored = (FM_TRANSFORM_ROTATE)18;
        private const FM_TRANSFORM_ROTATE RotateMode270Mirrored = (FM_TRANSFORM_ROTATE)34;
        #endregion

        public VideoTrack()
        {
            this.RotateMode = FM_TRANSFORM_ROTATE.FM_TRANSFORM_ROTATE_NONE;
        }

        #region Public methods

        /// <summary>
        /// Releases the delete interval and the main media source first; a failed release is only
        /// traced, and the field is still set to null. Then it releases each MediaSourceFile entry
        /// in both lists and nulls its slot. FormatCodec entries are left as they are.
        /// </summary>
        public override void Dispose()
        {
          
            try
            {
                Marshal.ReleaseComObject(DeleteInterval);
            }
            catch (Exception e)
            {
                Trace.WriteLineIf(App.ATraceSwitch.TraceError, e.ToString(), "VideoTrack");
            }
            DeleteInterval = null;
            try
            {
                Marshal.ReleaseComObject(MediaSource);
            }
            catch (Exception e)
            {
                Trace.WriteLineIf(App.ATraceSwitch.TraceError, e.ToString(), "VideoTrack");
            }
            MediaSource = null;

            for (int i = 0; i < m_CollectionSubtitles.Count; i++)
            {
               if (m_CollectionSubtitles[i] is MediaSourceFile)
               {
                    Marshal.ReleaseComObject(m_CollectionSubtitles[i]);
                    m_CollectionSubtitles[i] = null;
                }
            }

            for (int i = 0; i < m_CollectionAudioProps.Count; i++)
            {
                if (m_CollectionAudioProps[i] is MediaSourceFile)
                {
                    Marshal.ReleaseComObject(m_CollectionAudioProps[i]);
                    m_CollectionAudioProps[i] = null;
                }
            }
        }

        /// <summary>
        /// Creates the COM object inside a blocking Dispatcher.Invoke, so mediaSource is already
        /// set when Open runs. Each failed check throws a plain Exception with an empty message
        /// after tracing the reason.
        /// </summary>
        public static VideoTrack CreateVideoTrack(string fileName)
        {
            MediaSourceFile mediaSource = null;
            Application.Current.Dispatcher.Invoke(
                System.Windows.Threading.DispatcherPriority.Normal,
                (System.Threading.ThreadStart)(() =>
                {
                    mediaSource = (MediaSourceFile)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("6F4CD50A-D00D-4816-A908-652393DD3076")));
                }));

            if (mediaSource.Open(fileName) != 0)
            {
                Trace.WriteLineIf(App.ATraceSwitch.TraceWarning, "File can not be opened " + fileName, "VideoTrack");
                throw new Exception("");
            }
            // A file counts as video only if video track 0 returns a codec format.
            if (mediaSource.GetTrackCodecFormat(FM_TRACK_TYPE.VIDEO_COMPONENT, 0) == null)
            {
                Trace.WriteLineIf(App.ATraceSwitch.TraceWarning, "File has not video track " + fileName, "VideoTrack");
                throw new Exception("");
            }
            VideoTrack track = new VideoTrack();
            track.MediaSource = mediaSource as MediaSource;
            if (track.MediaSource == null)
            {
                Trace.WriteLineIf(App.ATraceSwitch.TraceError, "mediaSource is not MediaSource type", "VideoTrack");
                throw new Exception("");
            }
            track.InitTrack();

            
            // If MainView.CancelOperation was set while the track was being built, the new track
            // is disposed and null is returned, so callers must handle null.
            if (MainView.CancelOperation)
            {
                track.Dispose();
                return null;
            }
            return track;
        }
        #endregion

        #region Protected methods
        /// <summary>
        /// Runs once, after MediaSource has been set. It reads the file name and the original
        /// duration first, because the subtitle lookup and the title fall back on m_FileName.
        /// </summary>
        protected override void InitTrack()
        {
            m_FileName = (MediaSource as MediaSourceFile).FileName;
            m_OriginalDuration = MicroSecsToTimeSpanConverter.Convert(MediaSource.Duration);            
            // Init audio properties
            int audioCount = MediaSource.GetTrackCount(FM_TRACK_TYPE.AUDIO_COMPONENT);
            m_CollectionAudioProps = new List<object>();
            for (int i = 0; i < audioCount; i++)
            {
                // Using dynamic to use COM interfaces
                m_CollectionAudioProps.Add(MediaSource.GetTrackCodecFormat(FM_TRACK_TYPE.AUDIO_COMPONENT, i));
                // Only audio track 0 stays enabled. This matches the initial CurrentAudioIndex of
                // 0.
                if (i > 0)
                {
                    MediaSource.SetTrackEnabled(FM_TRACK_TYPE.AUDIO_COMPONENT, i, 0);
                }
            }
            // Example: two audio tracks give [fmt0, fmt1, null], which has a count of 3, and
            // SingleAudioTrack is false.
            m_CollectionAudioProps.Add(null);
            m_SingleAudioTrack = audioCount < 2;
            // -----

            // Init subtitles properties
            m_CollectionSubtitles = new List<object>();
            int subtitlesCount = MediaSource.GetTrackCount(FM_TRACK_TYPE.SUBTITLE_COMPONENT);
            for (int i = 0; i < subtitlesCount; i++)
            {
                m_CollectionSubtitles.Add((FormatCodecSubtitle)MediaSource.GetTrackCodecFormat(FM_TRACK_TYPE.SUBTITLE_COMPONENT, i));
            }

            try
            {
                List<string> collPathSubtitles = new List<string>();
                // Looks for sidecar subtitle files next to the source. For "movie.mkv" it checks
                // movie.srt, movie.ssa and movie.ass.
                if (File.Exists(m_FileName))
                {
                    collPathSubtitles.Add(Path.ChangeExtension(m_FileName, ".srt"));
                    collPathSubtitles.Add(Path.ChangeExtension(m_FileName, ".ssa"));
                    collPathSubtitles.Add(Path.ChangeExtension(m_FileName, ".ass"));
                }
                foreach (string subtitlePath in collPathSubtitles)
                {

                    if (File.Exists(subtitlePath))
                    {
                        // Each sidecar file is opened as its own media source on the dispatcher
                        // thread. It is kept only if it opens and reports at least one subtitle
                        // track.
                        Application.Current.Dispatcher.Invoke(
                          System.Windows.Threading.DispatcherPriority.Normal,
                          (System.Threading.ThreadStart)(() =>
                              {
                                  var externSubtitle = (MediaSourceFile)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("6F4CD50A-D00D-4816-A908-652393DD3076")));
                                  if (externSubtitle.Open(subtitlePath) == 0)
                                  {
                                      int subCount = externSubtitle.GetTrackCount(FM_TRACK_TYPE.SUBTITLE_COMPONENT);
                                      if (subCount > 0)
                                      {
                                          m_CollectionSubtitles.Add(externSubtitle);
                                      }
                                  }
                              })
                          );
                    }
                }
            }
            catch (Exception)
            {
            }
          
            // The trailing null entry is also the default selection: the index is set to Count - 1
            // on the next line.
            m_CollectionSubtitles.Add(null);

            m_CurrentSubtitleIndex = m_CollectionSubtitles.Count - 1;
            // -----

            // Init video properties and CurrentIndexAudio
            int videoCount = MediaSource.GetTrackCount(FM_TRACK_TYPE.VIDEO_COMPONENT);
            if (videoCount > 0)
            {
                // Track 0 supplies the bitrate, the size and the sample aspect. The display size
                // starts out equal to the original size.
                m_VideoProps = (FormatCodecVideo)MediaSource.GetTrackCodecFormat(FM_TRACK_TYPE.VIDEO_COMPONENT, 0);
                this.VideoBitrate = m_VideoProps.Bitrate;
                this.m_OriginalWidth = m_Width = m_VideoProps.Width;
                this.m_OriginalHeight = m_Height = m_VideoProps.Height;
                this.m_SampleAspectX = m_VideoProps.AspectX;
                this.m_SampleAspectY = m_VideoProps.AspectY;

                // workaround
                if (m_VideoProps.FrameAspectX > 0 && m_VideoProps.FrameAspectY > 0)
                {
                    // Grows one side so the size matches the frame aspect, using integer
                    // arithmetic. For example, 720x576 at 16:9 gives 576*16/9 = 1024, so the width
                    // becomes 1024. For 1920x800 at 16:9 the width already fits, so the height
                    // becomes 1920*9/16 = 1080.
                    if (m_Width < m_Height * m_VideoProps.FrameAspectX / m_VideoProps.FrameAspectY)
                        m_Width = m_Height * m_VideoProps.FrameAspectX / m_VideoProps.FrameAspectY;
                    else if (m_Height < m_Width * m_VideoProps.FrameAspectY / m_VideoProps.FrameAspectX)
                        m_Height = m_Width * m_VideoProps.FrameAspectY / m_VideoProps.FrameAspectX;
                }

                // Starts at 1, so only video track 0 stays enabled.
                for (int i = 1; i < videoCount; i++)
                {
                    MediaSource.SetTrackEnabled(FM_TRACK_TYPE.VIDEO_COMPONENT, i, (int)TM_TRACK_ENABLED.TM_TRACK_DISABLED);
                }

            }
            // m_CurrentAudioIndex is already 0 here, so the setter sees no change and toggles no
            // tracks.
            CurrentAudioIndex = 0;
            // -----
            try
            {
                // The title is the file name without its extension. If reading it from the COM
                // source throws, the cached m_FileName is used instead.
                m_Title = Path.GetFileNameWithoutExtension(((MediaSourceFile)MediaSource).FileName);
            }
            catch (Exception e)
            {
                m_Title = Path.GetFileNameWithoutExtension(m_FileName);
                Trace.WriteLineIf(App.ATraceSwitch.TraceError, "Exception : " + e.ToString(), "VideoTrack");
            }

            RotateMode = FM_TRANSFORM_ROTATE.FM_TRANSFORM_ROTATE_NONE;
            Application.Current.Dispatcher.Invoke(
               System.Windows.Threading.DispatcherPriority.Normal,
               (System.Threading.ThreadStart)(() =>
               {
                   // The delete-interval object is also created on the dispatcher thread, in the
                   // same way as the media sources.
                   DeleteInterval = (DeleteInterval)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("5D11BC2D-6B52-415B-AECC-5C73ECC54F8A")));
               }));
        }
        #endregion

        #region Public properties

        public List<object> CollectionSubtitles
        {
            get { return m_CollectionSubtitles; }
            set { m_CollectionSubtitles = value; }
        }

        public int CurrentSubtitleIndex
        {
            get { return m_CurrentSubtitleIndex; }
            set { m_CurrentSubtitleIndex = value; }
        }

        public List<object> CollectionAudioProps
        {
            get { return m_CollectionAudioProps; }
        }

        public bool SingleAudioTrack
        {
            get { return m_SingleAudioTrack; }
        }

        public int CurrentAudioIndex
        {
            get { return m_CurrentAudioIndex; }
            // Disables the old track and enables the new one only for FormatCodecAudio entries,
            // meaning embedded tracks of the main source. Null or MediaSourceFile entries change
            // no track state on the main source. Both the old and the new index must lie inside
            // the current list, or List indexing throws.
            set
            {
                if (m_CurrentAudioIndex != value)
                {
                    if (m_CollectionAudioProps[m_CurrentAudioIndex] != null && m_CollectionAudioProps[m_CurrentAudioIndex] is FormatCodecAudio)
                        (MediaSource as MediaSourceFile).SetTrackEnabled(FM_TRACK_TYPE.AUDIO_COMPONENT, m_CurrentAudioIndex, (int)TM_TRACK_ENABLED.TM_TRACK_DISABLED);
                    if (m_CollectionAudioProps[value] != null && m_CollectionAudioProps[value] is FormatCodecAudio)
                        (MediaSource as MediaSourceFile).SetTrackEnabled(FM_TRACK_TYPE.AUDIO_COMPONENT, value, (int)TM_TRACK_ENABLED.TM_TRACK_ENABLED);
                    m_CurrentAudioIndex = value;
                }
            }
        }

        public DeleteInterval DeleteInterval
        {
            get { return m_DeleteInterval; }
            set { m_DeleteInterval = value; }
        }

        public FormatCodecVideo VideoProps
        {
            get { return m_VideoProps; }
        }

        // workaround
        public override int Width
        {
            get
            {
                if (m_VideoProps != null)
                {
                    if ((m_RotateMode & FM_TRANSFORM_ROTATE.FM_TRANSFORM_ROTATE_90_DEG) == 0 &&
                        (m_RotateMode & FM_TRANSFORM_ROTATE.FM_TRANSFORM_ROTATE_270_DEG) == 0)
                        return m_Width;
                    else
                        return m_Height;   
                }
                return 2;
            }
            set { }
        }

        /// <summary>
        /// Same rotation swap as Width: it returns the stored width under a 90- or 270-degree
        /// rotation, and 2 without a video format.
        /// </summary>
        public override int Height
        {
            get
            {
                if (m_VideoProps != null)
                {
                    if ((m_RotateMode & FM_TRANSFORM_ROTATE.FM_TRANSFORM_ROTATE_90_DEG) == 0 &&
                        (m_RotateMode & FM_TRANSFORM_ROTATE.FM_TRANSFORM_ROTATE_270_DEG) == 0)
                        return m_Height;
                    else
                        return m_Width;
                }
                return 2;
            }
            set { }
        }

        /// <summary>
        /// Rotation-aware raw coded width, without the frame-aspect stretch InitTrack applies to
        /// the display size.
        /// </summary>
        public override int OriginalWidth
        {
            get
            {
                if (m_VideoProps != null)
                {
                    if ((m_RotateMode & FM_TRANSFORM_ROTATE.FM_TRANSFORM_ROTATE_90_DEG) == 0 &&
                        (m_RotateMode & FM_TRANSFORM_ROTATE.FM_TRANSFORM_ROTATE_270_DEG) == 0)
                        return m_OriginalWidth;
                    else
                        return m_OriginalHeight;
                }
                return 2;
            }
            set { }
        }

        public override int OriginalHeight
        {
            get 
            {
                if (m_VideoProps != null)
                {
                    if ((m_RotateMode & FM_TRANSFORM_ROTATE.FM_TRANSFORM_ROTATE_90_DEG) == 0 &&
                        (m_RotateMode & FM_TRANSFORM_ROTATE.FM_TRANSFORM_ROTATE_270_DEG) == 0)
                        return m_OriginalHeight;
                    else
                        return m_OriginalWidth;
                }
                return 2;
            }
            set { }
        }

        /// <summary>
        /// The sample aspect pair swaps under rotation along with the size, so the pixel shape
        /// follows the picture's turn.
        /// </summary>
        public override int SampleAspectX
        {
            get 
            {
                if (m_VideoProps != null)
                {
                    if ((m_RotateMode & FM_TRANSFORM_ROTATE.FM_TRANSFORM_ROTATE_90_DEG) == 0 &&
                        (m_RotateMode & FM_TRANSFORM_ROTATE.FM_TRANSFORM_ROTATE_270_DEG) == 0)
                        return m_SampleAspectX;
                    else
                        return m_SampleAspectY;
                }
                return 2;
            }
            set { }
        }

        public override int SampleAspectY
        {
            get
            {
                if (m_VideoProps != null)
                {
                    if ((m_RotateMode & FM_TRANSFORM_ROTATE.FM_TRANSFORM_ROTATE_90_DEG) == 0 &&
                        (m_RotateMode & FM_TRANSFORM_ROTATE.FM_TRANSFORM_ROTATE_270_DEG) == 0)
                        return m_SampleAspectY;
                    else
                        return m_SampleAspectX;
                }
                return 2;
            }
            set { }
        }

        /// <summary>
        /// Builds the rate from the video time base numerator and denominator. It reads
        /// m_VideoProps without a null check.
        /// </summary>
        public override Common.Presets.FrameRateStruct FrameRate
        {
            get { return new Common.Presets.FrameRateStruct(m_VideoProps.TimeBaseNum, m_VideoProps.TimeBaseDen); }
        }

        public override FormatCodecAudio AudioFormat
        {
            // A FormatCodecAudio entry is returned as it is. Any other non-null entry is treated
            // as a MediaSourceFile, and the format of its first audio track is returned. The
            // trailing null entry gives null.
            get
            {
                if (m_CollectionAudioProps.Count > 0)
                {
                    if (this.m_CollectionAudioProps[m_CurrentAudioIndex] != null)
                    {
                        if (this.m_CollectionAudioProps[m_CurrentAudioIndex] is FormatCodecAudio)
                        {

                            return m_CollectionAudioProps[m_CurrentAudioIndex] as FormatCodecAudio;
                        }
                        else
                        {
                            return (this.m_CollectionAudioProps[m_CurrentAudioIndex] as MediaSourceFile).GetTrackCodecFormat(FM_TRACK_TYPE.AUDIO_COMPONENT, 0) as FormatCodecAudio;
                        }
                    }
                    return null;
                }
                return null;
            }
            set
            {
                // Looks up the value by reference. IndexOf returns -1 when the value is absent,
                // which fails the range check and leaves the selection unchanged. A found index
                // goes through CurrentAudioIndex, so the track toggling runs.
                if (m_CollectionAudioProps[m_CurrentAudioIndex] != value)
                {
                    int ind = m_CollectionAudioProps.IndexOf(value);
                    if (ind < m_CollectionAudioProps.Count() && ind >= 0)
                        CurrentAudioIndex = ind;
                }
            }
        }

        public string FileName
        {
            get { return m_FileName; }
        }

        public FM_TRANSFORM_ROTATE RotateMode
        {
            get { return m_RotateMode; }

            set { m_RotateMode = value; }
        }

        public TimeSpan OriginalDuration
        {
            get { return m_OriginalDuration; }
        }
        
        public int Brightness { get; set; }

        public int Contrast { get; set; }

        public bool Stabilization { get; set; }

        public override TimeSpan Duration
        {
            // Temporarily puts this track's delete interval on the main source, reads the
            // duration, then puts back the source's previous interval. The result is therefore the
            // length after the deleted ranges are removed. The setter ignores any value.
            get
            {
                DeleteInterval _deleteInterval = (MediaSource as MediaSourceFile).GetDeleteInterval();
                (MediaSource as MediaSourceFile).SetDeleteInterval(m_DeleteInterval);
                TimeSpan span = MicroSecsToTimeSpanConverter.Convert(MediaSource.Duration);
                (MediaSource as MediaSourceFile).SetDeleteInterval(_deleteInterval);
                return span;
            }
            set
            { 
            }
        }

        #endregion

        #region UpdateImage methods

        public override void UpdateImage()
        {
            Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, "UpdateImage", "Track");
            bool bChangeAspect = false;
            // Only quarter-turn rotations, plain or mirrored, tell SetImage to change the aspect.
            switch (m_RotateMode)
            {
                case FM_TRANSFORM_ROTATE.FM_TRANSFORM_ROTATE_90_DEG:
                case FM_TRANSFORM_ROTATE.FM_TRANSFORM_ROTATE_270_DEG:
                case RotateMode90Mirrored:
                case RotateMode270Mirrored:
                    bChangeAspect = true;
                    break;
            }
            MediaSourceFile mediaSource = null;
            // Renders from a freshly opened source with the delete interval applied, so the main
            // source's state stays untouched. The source is released whether or not it opened.
            Application.Current.Dispatcher.Invoke(
                System.Windows.Threading.DispatcherPriority.Normal,
                (System.Threading.ThreadStart)(() =>
                {
                    mediaSource = (MediaSourceFile)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("6F4CD50A-D00D-4816-A908-652393DD3076")));
                }));
            if (mediaSource.Open(m_FileName) == 0)
            {
                mediaSource.SetDeleteInterval(m_DeleteInterval);
                this.SetImage(mediaSource, bChangeAspect);
            }
            Marshal.ReleaseComObject(mediaSource);
        }

        #endregion

        /// <summary>
        /// The setter then indexes the new list with the old index to disable a track before it
        /// enables curIndex. If curIndex equals the old index, nothing is toggled.
        /// </summary>
        public void UpdateAudioCollection(List<object> newAudioCollection, int curIndex)
        {
            m_CollectionAudioProps = newAudioCollection;
            CurrentAudioIndex = curIndex;
        }

        /// <summary>
        /// Replaces the list and sets the index directly. No track state is changed.
        /// </summary>
        public void UpdateSubtitlesCollection(List<object> newSubCollection, int curIndex)
        {
            m_CollectionSubtitles = newSubCollection;
            CurrentSubtitleIndex = curIndex;
        }
    }
    #endregion
}
