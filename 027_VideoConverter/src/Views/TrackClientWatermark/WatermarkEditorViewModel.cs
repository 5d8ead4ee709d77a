namespace VideoConverter.Views.TrackClientWatermark
{
    /// <summary>
    /// The watermark editor's model that the track view models take (URL tracks hand it on).
    /// </summary>
    public class WatermarkEditorViewModel
    {
    }
}
