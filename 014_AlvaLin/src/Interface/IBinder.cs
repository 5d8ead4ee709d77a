/*
 * Maps a video QualityInfo to the audio QualityInfo paired with it.
 */
namespace Interface
{
    public interface IBinder
    {
        AlvaLin.QualityInfo GetAudioInfoByVideo(AlvaLin.QualityInfo info);
    }
}
