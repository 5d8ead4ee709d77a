namespace ConverterCommon.Models.Tracks
{
    public interface ITrack
    {
    }
}
