namespace ConverterCommon.Models.Tracks
{
    public interface IVideoTrack : ITrack
    {
    }
}
