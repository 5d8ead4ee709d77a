namespace ConverterCommon.Models.Tracks
{
    public interface IVideoTrack : ITrack
    {
        FMMediaSourceLib.MediaSource MediaSource { get; }
        string Title { get; }
        int CurrentAudioIndex { get; }
        Subtitles.TrackSubtitles Subtitles { get; }
        FMTransformBaseLib.FM_TRANSFORM_ROTATE RotateMode { get; }
        bool IsEdited { get; }
        bool IsFrameCropped { get; }
        bool IsFrameCroppedManually { get; }
        System.Collections.Generic.List<object> CollectionAudioProps { get; }
        FMMediaSourceLib.DeleteInterval DeleteInterval { get; }
    }
}
