namespace VideoConverter.Views.TrackClientWatermark
{
    /// <summary>
    /// The track's own watermark window; the track view models take it (URL tracks hand it on).
    /// </summary>
    public interface ITrackClientWatermarkUiService
    {
    }
}
