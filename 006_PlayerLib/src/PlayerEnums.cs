namespace PlayerLib
{
    /// <summary>
    /// The control's play states.
    /// </summary>
    public enum PlayState
    {
        Stop,
        Pause,
        Play,
        Load,
        Playing = Play
    }

    public enum LoadState
    {
        Loading,
        Loaded,
        Closed
    }

    /// <summary>
    /// What the player does once the running seek or scene search is over.
    /// </summary>
    public enum ActionAfterSeek
    {
        None,
        Close,
        Stop,
        Pause,
        Play,
        StepBack,
        StepForward
    }

    /// <summary>
    /// The kind of state a StatusChange event of the control reports.
    /// </summary>
    public enum StateType
    {
        LoadState,
        PlayState,
        ErrorState,
        SeekStepState
    }

    public enum ErrState
    {
        NoErr,
        Abort,
        Fail,
        InvalidFileName,
        OutOfMemory,
        CannotConnect,
        CannotLoadSourceFilter,
        CannotRender,
        InvalidFileFormat,
        NotFound,
        UnknownFileType,
        UnsupportedStream,
        InvalidArgument,
        SeekFail,
        StepBackwardFail,
        SceneFail
    }

    /// <summary>
    /// SeekStepState values other than 0 (a finished seek or step).
    /// </summary>
    public enum StopType
    {
        SceneSearch = 1
    }
}
