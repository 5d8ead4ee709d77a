// Stand-in for the engine's FMMediaSourceLib COM library: the media source coclasses, with the members the program calls.
using System.Runtime.InteropServices;
using WelroTo;

namespace FMMediaSourceLib
{
    [ComImport, Guid("A1E0C3F1-0000-4000-8000-000000000001"), CoClass(typeof(MediaSourceClass))]
    public interface MediaSource : IMediaSourceStreams
    {
        string FileName { get; }
        int Open(string fileName);
        void Close();
        dynamic GetTrackCodecFormat(int trackType, int trackIndex);
        dynamic GetTrackCodecFormat(TrackTypeEnum trackType, int trackIndex);
        int GetTrackCount(int trackType);
        int GetTrackCount(MediaSourceTrackTypes trackType);
        int GetTrackCount(FM_TRACK_TYPE trackType);
        dynamic GetTrackCodecFormat(FM_TRACK_TYPE trackType, int trackIndex);
        void SetTrackEnabled(FM_TRACK_TYPE trackType, int trackIndex, int enabled);
        void GetTrackIndex(int position, out int trackType, out int trackNumber);
        void SetTrackEnabled(int trackType, int trackIndex, int enabled);
        void SetTrackCompressed(int trackType, int trackIndex, int compressed);
        void SetTrackTransform(int trackType, int trackIndex, [MarshalAs(UnmanagedType.IUnknown)] object transform);
        dynamic GetTrackTransform(int trackType, int trackIndex);
        void SetDeleteInterval([MarshalAs(UnmanagedType.IUnknown)] object deleteInterval);
        DeleteInterval GetDeleteInterval();
        dynamic GetFormat();
    }

    [ComImport, Guid("D277BB23-C17D-49C3-9991-052911DBF47A"), CoClass(typeof(MediaSourceFileClass))]
    public interface MediaSourceFile : MediaSourceStreams { }

    [ComImport, Guid("A1E0C3F1-0000-4000-8000-000000000003"), CoClass(typeof(MediaSourceImageClass))]
    public interface MediaSourceImage : MediaSource
    {
        sbyte PanoramaEnabled { get; set; }
        object Read();
        void SetSizeBySampleAspect(int width, int height, int sampleAspectX, int sampleAspectY);
        void SetSizeByFrameAspect(int width, int height, int frameAspectX, int frameAspectY);
        void SetPanoramaParams(int startX, int startY, int startZoom, int endX, int endY, int endZoom);
    }

    [ComImport, Guid("A1E0C3F1-0000-4000-8000-000000000004"), CoClass(typeof(MediaSourceJoinClass))]
    public interface MediaSourceJoin : MediaSource
    {
        void Add([MarshalAs(UnmanagedType.IUnknown)] object source, FM_TRANSITION transition, long transitionTime);
    }

    [ComImport, Guid("A1E0C3F1-0000-4000-8000-000000000005"), CoClass(typeof(MediaSourceSyncReaderClass))]
    public interface MediaSourceSyncReader : MediaSourceStreams, IMediaSourceSyncReader
    {
        void RemoveTrack(int trackType, int trackNumber);
    }

    [ComImport, Guid("A1E0C3F1-0000-4000-8000-000000000006"), CoClass(typeof(MediaSourceStreamsClass))]
    public interface MediaSourceStreams : MediaSource
    {
        void Lock();
        void Unlock();
        void Update();
    }

    [ComImport, Guid("A1E0C3F1-0000-4000-8000-000000000007"), CoClass(typeof(MediaSourceAudioSilenceClass))]
    public interface MediaSourceAudioSilence : MediaSource, IMediaSourceAudioSilence { }

    [ComImport, Guid("A1E0C3F1-0000-4000-8000-000000000008"), CoClass(typeof(MediaSourceCacheClass))]
    public interface MediaSourceCache : MediaSource
    {
        void SetSource([MarshalAs(UnmanagedType.IUnknown)] object source);
        void ThreadStart();
    }

    [ComImport, Guid("A1E0C3F1-0000-4000-8000-000000000009"), CoClass(typeof(MediaSourceDravotoClass))]
    public interface MediaSourceDravoto : MediaSource
    {
        void SetSizeBySampleAspect(int width, int height, int sampleAspectX, int sampleAspectY);
    }

    [ComImport, Guid("A1E0C3F1-0000-4000-8000-00000000000A"), CoClass(typeof(DeleteIntervalClass))]
    public interface DeleteInterval : IDeleteInterval
    {
        DeleteInterval CreateCopy();
        long Source2Result(long time);
        long Result2Source(long time);
        int UndoCount();
        void GetIntervals(out int count, System.IntPtr isExcept, System.IntPtr beginTimes, System.IntPtr endTimes);
    }

    public class MediaSourceClass : MediaSourceBase, MediaSource { }
    public class MediaSourceFileClass : MediaSourceBase, MediaSourceFile
    {
        /// <summary>
        /// A file in which MediaInfo finds no video or audio stream fails to open, as in the engine.
        /// </summary>
        public override int Open(string fileName) { return base.Open(fileName) != 0 || GetTrackCount(16 | 32) == 0 ? 1 : 0; }
    }

    public class MediaSourceStreamsClass : MediaSourceBase, MediaSourceStreams { }
    public class MediaSourceAudioSilenceClass : MediaSourceBase, MediaSourceAudioSilence { }
    public class MediaSourceDravotoClass : MediaSourceBase, MediaSourceDravoto { }
}
