// Stand-in for the engine's FMMediaSourceLib COM library: the file source's track calls that TrackDownloaderLib makes.
namespace FMMediaSourceLib
{
    public interface IMediaSourceFile
    {
        int Open(string fileName);
        void Close();
        object GetTrackCodecFormat(int trackType, int trackIndex);
        int GetTrackCount(int trackTypes);
        void GetTrackIndex(int position, out int trackType, out int trackIndex);
        void SetTrackEnabled(int trackType, int trackIndex, int enabled);
        void SetTrackCompressed(int trackType, int trackIndex, int compressed);
    }
}
